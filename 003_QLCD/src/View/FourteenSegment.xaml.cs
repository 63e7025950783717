/*
 * Lets the user select Path segments of a segment-display control and spaces those segments apart.
 * Clicks set SelectedPath or, with Ctrl held, toggle entries in SelectedPaths. The SelectedPath
 * callback adds each new selection to that collection and clears it on null. Changes to the
 * collection are forwarded to the AddMuiltSelectPath and DelMuiltSelectPath extensions.
 * SegmentInterval, bound two-way to the DataContext, shifts named segments by the change from its
 * last applied value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.SimutlorData.IconBaseData;

namespace Q_LCD.View
{
    /// <summary>
    /// Interaction logic for FourteenSegment.xaml
    /// </summary>
    public partial class FourteenSegment : UserControl, IPathSegmentControl
    {
        #region Dependency property

        #region SelectedPath
        public static readonly DependencyProperty SelectedPathProperty =
         DependencyProperty.Register("SelectedPath", typeof(Path), typeof(FourteenSegment),
             new PropertyMetadata(null, OnSelectPathChange));

        public Path SelectedPath
        {
            get { return (Path)GetValue(SelectedPathProperty); }
            set { SetValue(SelectedPathProperty, value); }
        }
        /// <summary>
        /// Clearing SelectedPath empties the multi-selection, and any other value is appended
        /// unless already present; re-assigning the same value does not reach this callback.
        /// </summary>
        private static void OnSelectPathChange(DependencyObject d,
                                                  DependencyPropertyChangedEventArgs e)
        {
            IPathSegmentControl segment = d as IPathSegmentControl;
            IList list = segment == null ? null : segment.MuiltiSelectedPath;
            if (list == null) return;
            Path path = e.NewValue as Path;
            if (path == null)
            {
                segment.ClearAllSelectPath();
                return;
            }
            if (list.Contains(path))
                return;
            list.Add(path);
        }

        #endregion

        #region Size

        public static readonly DependencyProperty SegmentIntervalProperty = DependencyProperty.Register(
           "SegmentInterval", typeof(double), typeof(FourteenSegment), new FrameworkPropertyMetadata(0.0, OnSegmentIntervalChanged));

        public double SegmentInterval
        {
            get { return (double)GetValue(SegmentIntervalProperty); }
            set { SetValue(SegmentIntervalProperty, value); }
        }
        /// <summary>
        /// Starts at 0.0, matching the registered default, so the first accepted value shifts
        /// segments by its full amount.
        /// </summary>
        private double appliedSegmentInterval;

        private static void OnSegmentIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is IPathSegmentControl))
                return;
            List<Path> listPath = d.FindLogicalChildren<Path>();
            double temp = (double)e.NewValue;
            // A value above 3 returns before the applied value is stored, so no segment moves, and
            // the next accepted value is measured from the last one applied.
            if (temp > 3) return;
            // Segments move by the difference from the previously applied value. For example, 1.0 to 1.5
            // shifts each by 0.5, and going back to 1.0 shifts by -0.5.
            FourteenSegment control = (FourteenSegment)d;
            double subtraction = temp - control.appliedSegmentInterval;
            control.appliedSegmentInterval = temp;
            foreach (Path path in listPath)
            {
                // A, D, G1 and G2 are shifted with PathHorizontal and B, C, E and F with
                // PathVertical; paths with other names are left alone.
                switch (path.Name)
                {
                    case "A":
                    case "D":
                    case "G1":
                    case "G2":
                        path.PathHorizontal(subtraction);
                        break;
                    case "B":
                    case "C":
                    case "E":
                    case "F":
                        path.PathVertical(subtraction);
                        break;
                }
            }
        }
        #endregion

        #endregion

        #region Multi Select

        public ObservableCollection<Path> SelectedPaths
        {
            get { return (ObservableCollection<Path>)GetValue(SelectedPathsProperty); }
            set { SetValue(SelectedPathsProperty, value); }
        }

        public static readonly DependencyProperty SelectedPathsProperty =
    DependencyProperty.Register("SelectedPaths", typeof(ObservableCollection<Path>), typeof(FourteenSegment),
        new PropertyMetadata(null, OnSelectPathsChange));

        /// <summary>
        /// When the collection is replaced, the old one is unsubscribed and its items go to
        /// DelMuiltSelectPath, and the new one is subscribed and its items go to
        /// AddMuiltSelectPath.
        /// </summary>
        private static void OnSelectPathsChange(DependencyObject d,
                                         DependencyPropertyChangedEventArgs e)
        {
            ObservableCollection<Path> path = e.OldValue as ObservableCollection<Path>;
            if (path != null)
            {
                path.CollectionChanged -= SelectedPaths_CollectionChanged;
                path.ToList().DelMuiltSelectPath();
            }
            ObservableCollection<Path> newValue = e.NewValue as ObservableCollection<Path>;
            if (newValue != null)
            {
                newValue.CollectionChanged += SelectedPaths_CollectionChanged;
                newValue.ToList().AddMuiltSelectPath();
            }
        }

        private static void SelectedPaths_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Other actions such as Reset or Replace are not forwarded, so items must leave
            // through Remove for DelMuiltSelectPath to see them.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    e.NewItems.AddMuiltSelectPath();
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    e.OldItems.DelMuiltSelectPath();
                    break;
            }
        }
        #endregion

        public FourteenSegment()
        {
            InitializeComponent();
            // Gives each control its own collection, since the registered default is null; the
            // setter triggers the subscription in OnSelectPathsChange.
            SelectedPaths = new ObservableCollection<Path>();
            // Without a Source, this binding resolves SegmentInterval against the DataContext and
            // pushes each local change back at once.
            Binding binding = new Binding
            {
                Path = new PropertyPath("SegmentInterval"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            SetBinding(SegmentIntervalProperty, binding);
        }

        public void SetSelectedPath(Path path)
        {
            SelectedPath = path;
        }

        public IList MuiltiSelectedPath
        {
            get { return SelectedPaths; }
        }

        public void ClearAllSelectPath()
        {
            // A copy is enumerated so that removing from SelectedPaths inside the loop is allowed,
            // and each removal raises a Remove notification.
            foreach (Path path in SelectedPaths.ToList())
            {
                SelectedPaths.Remove(path);
            }
        }

        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Path path = sender as Path;
            if (path == null)
                return;
            if (e.RightButton == MouseButtonState.Pressed)
                return;
            if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                ClearAllSelectPath();
                if (SelectedPath == path)
                    path = null;
                SelectedPath = path;
                return;
            }
            // With Ctrl held, clicking a path already in the list drops it and falls back to the
            // last remaining path, or to null when the list becomes empty, which clears the
            // selection.
            if (SelectedPaths.Contains(path))
            {
                SelectedPaths.Remove(path);
                path = SelectedPaths.Count > 0 ? SelectedPaths.Last() : null;
            }
            // No change callback fires when SelectedPath already equals the path, so the path is
            // put into SelectedPaths here when missing.
            if (path != null && SelectedPath == path && !SelectedPaths.Contains(path))
                SelectedPaths.Add(path);
            SelectedPath = path;
        }
    }
}
