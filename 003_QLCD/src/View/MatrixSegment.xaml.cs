/*
 * A dot-matrix control that rebuilds its grid of cell paths from a MatrixSegmentModel whenever the
 * DataContext, RowCount or ColumnCount changes. Selection follows the same rules as the other
 * segment controls. SelectedPath is the current cell, and SelectedPaths is the set, which the
 * SelectedPath callback fills or empties. Each add to or removal from the set is reported through
 * the AddMuiltSelectPath and DelMuiltSelectPath extensions. A rebuild clears the selection first,
 * so discarded cells are reported removed.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Q_LCD.Core.Dependency;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;

namespace Q_LCD.View
{
    /// <summary>
    /// A dot matrix; its DataContext is a MatrixSegmentModel. One path per cell, named X{x}Y{y},
    /// is built from the model's PathModels and built again when RowCount or ColumnCount changes.
    /// The Uid orders the cells column by column, the order in which they are mapped.
    /// </summary>
    public partial class MatrixSegment : UserControl, IPathSegmentControl
    {
        /// <summary>
        /// Every cell path draws this one 10×10 square geometry.
        /// </summary>
        private static readonly Geometry CellGeometry = Geometry.Parse("M0,0 L10,0 L10,10 L0,10 Z");

        public static readonly DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedPath",
            typeof(Path), typeof(MatrixSegment), new PropertyMetadata(null, OnSelectPathChange));

        public Path SelectedPath
        {
            get { return (Path)GetValue(SelectedPathProperty); }
            // Outside code selects a cell through SetSelectedPath.
            private set { SetValue(SelectedPathProperty, value); }
        }

        public ObservableCollection<Path> SelectedPaths { get; } = new ObservableCollection<Path>();

        public IList MuiltiSelectedPath
        {
            get { return SelectedPaths; }
        }

        public MatrixSegment()
        {
            InitializeComponent();
            // The collection lasts as long as the control, so it is hooked once here. A Reset
            // carries no NewItems or OldItems and so reports nothing, which is why
            // ClearAllSelectPath removes cells one at a time.
            SelectedPaths.CollectionChanged += (sender, e) =>
            {
                if (e.NewItems != null) e.NewItems.AddMuiltSelectPath();
                if (e.OldItems != null) e.OldItems.DelMuiltSelectPath();
            };
            DataContextChanged += MatrixSegment_DataContextChanged;
        }

        /// <summary>
        /// The PropertyChanged hook moves from the old model to the new one, so a replaced model
        /// stops triggering rebuilds. A DataContext that is not a MatrixSegmentModel still
        /// rebuilds, leaving the grid empty.
        /// </summary>
        private void MatrixSegment_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is MatrixSegmentModel oldModel)
                oldModel.PropertyChanged -= Model_PropertyChanged;
            if (e.NewValue is MatrixSegmentModel newModel)
                newModel.PropertyChanged += Model_PropertyChanged;
            BuildPaths();
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RowCount" || e.PropertyName == "ColumnCount")
                BuildPaths();
        }

        private void BuildPaths()
        {
            // Clearing the selection before the children are removed reports the old cells through
            // DelMuiltSelectPath while they still exist.
            ClearAllSelectPath();
            SelectedPath = null;
            MatrixGrid.Children.Clear();
            if (!(DataContext is MatrixSegmentModel model))
                return;
            // With a zero count the loops do not run and the grid stays empty.
            MatrixGrid.Rows = model.RowCount;
            MatrixGrid.Columns = model.ColumnCount;
            // UniformGrid fills row by row.
            for (int y = 0; y < model.RowCount; y++)
            {
                for (int x = 0; x < model.ColumnCount; x++)
                {
                    // In the Uid, x and y are each zero-padded to four digits, x first. For
                    // example, x=3, y=12 gives "00030012", so sorting Uids as strings orders the
                    // cells column by column while the counts stay under 10000.
                    var path = new Path
                    {
                        Name = $"X{x}Y{y}",
                        Uid = $"{x:D4}{y:D4}",
                        Data = CellGeometry,
                        Margin = new Thickness(1),
                        DataContext = model[x, y]
                    };
                    // The binding resolves against the cell model set as the path's DataContext.
                    path.SetBinding(SegmentProperty.SegmentSelectColorProperty, new Binding("SelectedColor"));
                    path.MouseDown += Path_MouseLeftButtonDown;
                    MatrixGrid.Children.Add(path);
                }
            }
        }

        private static void OnSelectPathChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null path empties the set; a new path is added unless it is already present.
            var control = (MatrixSegment)d;
            var path = e.NewValue as Path;
            if (path == null)
                control.ClearAllSelectPath();
            else if (!control.SelectedPaths.Contains(path))
                control.SelectedPaths.Add(path);
        }

        public void SetSelectedPath(Path path)
        {
            SelectedPath = path;
        }

        public void ClearAllSelectPath()
        {
            // The loop removes cells from a copy so that each removal raises its own Remove event.
            foreach (var path in SelectedPaths.ToList())
            {
                SelectedPaths.Remove(path);
            }
        }

        /// <summary>
        /// Same selection rules as the other segment controls: a plain click selects one cell or
        /// deselects the current one, Ctrl adds or drops a cell.
        /// </summary>
        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Path path)) return;
            if (e.RightButton == MouseButtonState.Pressed) return;
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                ClearAllSelectPath();
                // The set is cleared but SelectedPath is not, so clicking the current cell again
                // deselects it. For example, clicking X0Y0 twice selects it and then leaves
                // nothing selected.
                SelectedPath = SelectedPath == path ? null : path;
                return;
            }
            if (SelectedPaths.Contains(path))
            {
                SelectedPaths.Remove(path);
                // A Ctrl-click on a selected cell drops it and makes the last remaining cell
                // current, or none.
                path = SelectedPaths.Count > 0 ? SelectedPaths.Last() : null;
            }
            // Setting SelectedPath to the value it already has raises no callback, so a current
            // cell missing from the set is added here.
            if (path != null && SelectedPath == path && !SelectedPaths.Contains(path))
                SelectedPaths.Add(path);
            // A different cell reaches the set through OnSelectPathChange, and null empties it.
            SelectedPath = path;
        }
    }
}
