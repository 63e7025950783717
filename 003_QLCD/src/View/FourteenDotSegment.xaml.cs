/*
 * Handles selection and spacing for a segment-display control whose segments are Path elements. A
 * plain click sets SelectedPath, and a Ctrl-click toggles a path in SelectedPaths. The
 * SelectedPath callback keeps that collection in step: it adds each new selection and clears
 * everything on null. Each Add or Remove in SelectedPaths is handed to the AddMuiltSelectPath or
 * DelMuiltSelectPath extensions. SegmentInterval is bound two-way to the DataContext and moves
 * named segments by the difference from the value last applied.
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
    /// Interaction logic for FourteenDotSegment.xaml 
    /// </summary>
    public partial class FourteenDotSegment : UserControl, IPathSegmentControl
    {
       #region Dependency property

        #region SelectedPath
        public static readonly DependencyProperty SelectedPathProperty =
         DependencyProperty.Register("SelectedPath", typeof(Path), typeof(FourteenDotSegment),
             new PropertyMetadata(null, OnSelectPathChange));

        public Path SelectedPath
        {
            get { return (Path)GetValue(SelectedPathProperty); }
            set { SetValue(SelectedPathProperty, value); }
        }
        /// <summary>
        /// A non-null value is added to the multi-selection if it is absent, so the current path is
        /// normally also in SelectedPaths; null clears the whole multi-selection. Assigning the
        /// same path again raises no callback.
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
           "SegmentInterval", typeof(double), typeof(FourteenDotSegment), new FrameworkPropertyMetadata(0.0, OnSegmentIntervalChanged));

        public double SegmentInterval
        {
            get { return (double)GetValue(SegmentIntervalProperty); }
            set { SetValue(SegmentIntervalProperty, value); }
        }
        // Last interval actually applied to the segment positions.
        private double appliedSegmentInterval;

        private static void OnSegmentIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is IPathSegmentControl))
                return;
            List<Path> listPath = d.FindLogicalChildren<Path>();
            double temp = (double)e.NewValue;
            // Values above 3 are dropped without updating appliedSegmentInterval, so the next
            // accepted value is measured from the last one applied: 1.0, then 4.0 (ignored), then
            // 2.0 shifts by 1.0.
            if (temp > 3) return;
            // Shift is the new value minus the last applied one. For example, 0.5 to 2.0 moves each segment
            // by 1.5.
            FourteenDotSegment control = (FourteenDotSegment)d;
            double subtraction = temp - control.appliedSegmentInterval;
            control.appliedSegmentInterval = temp;
            foreach (Path path in listPath)
            {
                // Paths named A, D, G1 and G2 move horizontally, and B, C, E and F move
                // vertically; any other path keeps its place.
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
    DependencyProperty.Register("SelectedPaths", typeof(ObservableCollection<Path>), typeof(FourteenDotSegment),
        new PropertyMetadata(null, OnSelectPathsChange));

        /// <summary>
        /// Detaches from the old collection and passes its items to DelMuiltSelectPath, then
        /// attaches to the new one and passes its current items to AddMuiltSelectPath. The handler
        /// is static, so the removal matches the delegate that was added.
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
            // Only Add and Remove are forwarded; Reset, Replace and Move reach neither extension,
            // so ClearAllSelectPath removes items one at a time instead of calling Clear.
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

        public FourteenDotSegment()
        {
            InitializeComponent();
            // The registered default is null, so each control gets its own collection here; the
            // assignment runs OnSelectPathsChange, which subscribes to it.
            SelectedPaths = new ObservableCollection<Path>();
            // With no Source, this binds to SegmentInterval on the control's DataContext, and
            // TwoWay writes local changes back there.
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
            // Iterates over a copy because the loop changes the collection, and each Remove raises
            // its own notification.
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
            // A plain click replaces the selection: clicking the current path deselects it, since
            // null clears everything, and clicking another path selects it alone.
            if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                ClearAllSelectPath();
                if (SelectedPath == path)
                    path = null;
                SelectedPath = path;
                return;
            }
            // Ctrl-clicking a selected path removes it and makes the last remaining one current:
            // with [A, B] and B current, Ctrl-clicking B leaves [A] with A current.
            if (SelectedPaths.Contains(path))
            {
                SelectedPaths.Remove(path);
                path = SelectedPaths.Count > 0 ? SelectedPaths.Last() : null;
            }
            // Assigning SelectedPath its current value raises no callback, so a current path
            // missing from SelectedPaths is added here directly.
            if (path != null && SelectedPath == path && !SelectedPaths.Contains(path))
                SelectedPaths.Add(path);
            SelectedPath = path;
        }
    }
}
