/*
 * Lets the user pick Path shapes by left click and keeps two dependency properties in step:
 * SelectedPath is the current shape and SelectedPaths is the multi-selection built with Ctrl. The
 * SelectedPath callback appends the new shape to SelectedPaths or, on null, empties it. Additions
 * and removals on the collection are passed to SegmentMethod through a static handler attached to
 * each assigned collection. SegmentInterval, bound two-way to the DataContext, moves the
 * horizontal and vertical lettered segments by how much the interval changed since it was last
 * applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Q_LCD.Core.Utilities;
using Q_LCD.Model;
using Q_LCD.Model.SimutlorData.IconBaseData;

namespace Q_LCD.View
{
    /// <summary>
    /// SevenSegment.xaml 的交互逻辑
    /// </summary>
    public partial class SevenSegment : UserControl,IPathSegmentControl
    {
        public static readonly DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedPath", typeof(Path), typeof(SevenSegment), new PropertyMetadata(null, OnSelectPathChange));
        public Path SelectedPath
        {
            get { return (Path)GetValue(SelectedPathProperty); }
            set { SetValue(SelectedPathProperty, value); }
        }


        /// <summary>
        /// Makes every non-null SelectedPath a member of SelectedPaths, adding it only if absent. A
        /// null value clears the multi-selection, and the callback returns early if SelectedPaths
        /// is null.
        /// </summary>
        private static void OnSelectPathChange(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            
            var segment = d as IPathSegmentControl;
            if (segment == null)
                return;
            else
            {
                var muiltPath = segment.MuiltiSelectedPath;
                if (muiltPath == null)
                    return;
                Path path = e.NewValue as Path;
                if (path == null)
                {
                    // Reached when a plain click deselects the current shape or the selection is
                    // set to null from outside.
                    segment.ClearAllSelectPath();
                    return;
                }
                else
                {
                    if (muiltPath.Contains(path))
                        return;
                    else
                    {
                        muiltPath.Add(path);
                        return;
                    }
                }
            }
        }

        public static readonly DependencyProperty SegmentIntervalProperty = DependencyProperty.Register("SegmentInterval", typeof(double), typeof(SevenSegment),new FrameworkPropertyMetadata((double)0,OnSegmentIntervalChanged));
        public double SegmentInterval
        {
            get { return (double)GetValue(SegmentIntervalProperty); }
            set { SetValue(SegmentIntervalProperty, value); }
        }

        // Interval the segments were last shifted to; values above 3 are never applied.
        private double lastAppliedSegmentInterval = 0;

        /// <summary>
        /// Uses the delta from the last applied interval so each change moves shapes only by the
        /// difference. Example: last applied 1.5, new 0.5 gives offset -1, and 0.5 becomes the
        /// applied value.
        /// </summary>
        private static void OnSegmentIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is IPathSegmentControl))
                return;
            else
            {
                var segments = UiHelpers.FindLogicalChildren<Path>(d);
                // Any value above 3 returns before the stored interval changes, so the next
                // accepted value is measured from the last one actually applied.
                if ((double)e.NewValue > 3)
                    return;
                else
                {

                    var owner = (SevenSegment)d;
                    double offset = (double)e.NewValue - owner.lastAppliedSegmentInterval;
                    owner.lastAppliedSegmentInterval = (double)e.NewValue;

                    foreach (var item in segments)
                    {
                        // Names A, D and G go to PathHorizontal, and B, C, E and F go to
                        // PathVertical. A Path with any other name is left untouched.
                        switch (item.Name)
                        {
                            case "A":
                            case "D":
                            case "G":
                                SegmentMethod.PathHorizontal(item, offset);
                                break;
                            case "B":
                            case "C":
                            case "E":
                            case "F":
                                SegmentMethod.PathVertical(item, offset);
                                break;
                        } 
                    }
                    
                }
            }
        }

        public static readonly DependencyProperty SelectedPathsProperty = DependencyProperty.Register("SelectedPaths", typeof(System.Collections.ObjectModel.ObservableCollection<Path>), typeof(SevenSegment), new PropertyMetadata(null, OnSelectPathsChange));
        public System.Collections.ObjectModel.ObservableCollection<Path> SelectedPaths
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<Path>)GetValue(SelectedPathsProperty); }
            set { SetValue(SelectedPathsProperty, value); }
        }

        /// <summary>
        /// On each collection swap, the old collection is unhooked and its items passed to
        /// DelMuiltSelectPath, then the new one is hooked and its items passed to
        /// AddMuiltSelectPath.
        /// </summary>
        private static void OnSelectPathsChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            
            var oldCollection = e.OldValue as System.Collections.ObjectModel.ObservableCollection<Path>;
            if (oldCollection!=null)
            {
                oldCollection.CollectionChanged-=SelectedPaths_CollectionChanged;
                SegmentMethod.DelMuiltSelectPath(oldCollection.ToList());
            }

            var newCollection = e.NewValue as System.Collections.ObjectModel.ObservableCollection<Path>;
            if (newCollection!=null)
            {
                newCollection.CollectionChanged +=SelectedPaths_CollectionChanged;
                SegmentMethod.AddMuiltSelectPath(newCollection.ToList());
            }
        }

        /// <summary>
        /// One static handler serves every instance and uses only the event's items. Replace, Move
        /// and Reset are not forwarded, so only item-by-item adds and removes reach SegmentMethod.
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
                default:
                    return;
            }
        }
        public void SetSelectedPath(Path path)
        {
            SelectedPath = path;
        }

        /// <summary>
        /// Non-generic view of SelectedPaths used by the static SelectedPath callback through
        /// IPathSegmentControl.
        /// </summary>
        public IList MuiltiSelectedPath
        {
            get
            {
                return SelectedPaths;
            }
        }
        /// <summary>
        /// Removes from a snapshot, since changing the collection while enumerating it would throw.
        /// Removing singly makes each item produce a forwarded Remove event rather than one
        /// unhandled Reset.
        /// </summary>
        public void ClearAllSelectPath()
        {
            var clearPath = SelectedPaths.ToList();
            foreach (var item in clearPath)
            {
                SelectedPaths.Remove(item);
            }
        }



      

        /// <summary>
        /// Each control creates its own SelectedPaths, which also attaches the collection handler.
        /// SegmentInterval is then bound two-way to a SegmentInterval source on the DataContext,
        /// with the source updated on every property change.
        /// </summary>
        public SevenSegment()
        {
            InitializeComponent();
           SelectedPaths = new System.Collections.ObjectModel.ObservableCollection<Path>();
           Binding binding = new Binding("SegmentInterval") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
           this.SetBinding(SegmentIntervalProperty, binding); 
        }

        /// <summary>
        /// Without Ctrl, a click selects only the clicked shape, or nothing if it was already
        /// current. With Ctrl, the shape is toggled in SelectedPaths and the current shape becomes
        /// the last remaining one.
        /// </summary>
        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Path)
            {

                // Ignores the left press if the right button is held at the same time.
                if (e.RightButton == MouseButtonState.Pressed) return;

                Path path = sender as Path;

                if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                {
                     // Empties the multi-selection first, so the SelectedPath assignment below
                     // leaves at most the clicked shape selected.
                     ClearAllSelectPath();
                     path = (SelectedPath == path) ? null : path;
                     this.SelectedPath = path;
                }
                else
                {
                     if (SelectedPaths.Contains(path))
                     {
                         SelectedPaths.Remove(path);
                         // Example: with [C, D] selected and D current, Ctrl-clicking C removes
                         // it; D is still current and contained, so nothing else changes.
                         path = (SelectedPaths.Count > 0) ? SelectedPaths.Last() : null;
                     }
                    // A same-value SelectedPath assignment fires no callback, so the current shape
                    // is added here if the collection lost it. A new shape is added by the
                    // callback when SelectedPath changes.
                    if(path!=null&&(SelectedPath == path))
                    if(!SelectedPaths.Contains(path))
                    SelectedPaths.Add(path);
                    this.SelectedPath = path;
                }

            }
        }


    }
}
