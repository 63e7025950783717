/*
 * Records framework elements added to or removed from the items of a CustomSegment's
 * CustomItemsControl. Redo repeats the recorded action and Undo reverses it; each branch marks the
 * segment's CustomSegmentModel dirty, changes the Items collection element by element, and then
 * asks the editing view model to update the view. Any action other than Add or Remove does
 * nothing.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.View;
using Q_LCD.ViewModel;

namespace Q_LCD.Model.UndoRedo.Data
{
    internal class UndoRedoCutomItems : IUndoRedo
    {
       

        /// <summary>
        /// The sender is taken as CustomSegmentEditViewModel but stored as object, so the branches
        /// cast it back with as; a null sender only skips the view update.
        /// </summary>
        public UndoRedoCutomItems(CustomSegmentEditViewModel sender, CustomSegment customSegment, IList<FrameworkElement> dataInfo, NotifyCollectionChangedAction action, string name)
        {
            Name = name;
            Sender = sender;
            CustomSegment = customSegment;
            DataInfo = dataInfo;
            Action = action;
        }
        public string Name{ get; }

        public object Sender { get; }
        public CustomSegment CustomSegment { get; }
        public IList<FrameworkElement> DataInfo { get; }
        public NotifyCollectionChangedAction Action { get; }
        public void Redo()
        {
            switch (Action)
            {
                // DataContext is cast with as and used at once, so it must be a CustomSegmentModel
                // or the branch throws NullReferenceException.
                case NotifyCollectionChangedAction.Add: {
                    var customSegment = CustomSegment;
                    (CustomSegment.DataContext as CustomSegmentModel).IsDirty = true;
                    foreach (FrameworkElement frameworkElement in DataInfo)
                    {
                        // Adding to Items directly requires that the control's ItemsSource is not
                        // in use; WPF throws InvalidOperationException otherwise.
                        customSegment.CustomItemsControl.Items.Add(frameworkElement);
                    }
                    (Sender as CustomSegmentEditViewModel)?.UndoRedoUpdateView(customSegment);

                    break;

                }
                case NotifyCollectionChangedAction.Remove:
                {
                    var customSegment = CustomSegment;
                    (CustomSegment.DataContext as CustomSegmentModel).IsDirty = true;
                    foreach (FrameworkElement frameworkElement in DataInfo)
                        {
                            customSegment.CustomItemsControl.Items.Remove(frameworkElement);
                        }
                        (Sender as CustomSegmentEditViewModel)?.UndoRedoUpdateView(customSegment);
                        break;
                }
            }
        }


        /// <summary>
        /// Undo mirrors Redo: an Add record removes its elements and a Remove record adds them
        /// back, appended after the current items rather than at their former positions.
        /// </summary>
        public void Undo()
        {
            switch (Action)
            {
                case NotifyCollectionChangedAction.Add: {
                    var customSegment = CustomSegment;
                     (CustomSegment.DataContext as CustomSegmentModel).IsDirty = true;
                    foreach (FrameworkElement frameworkElement in DataInfo)
                    {
                        customSegment.CustomItemsControl.Items.Remove(frameworkElement);
                    }

                    (Sender as CustomSegmentEditViewModel)?.UndoRedoUpdateView(customSegment);
                    break;

                }
                case NotifyCollectionChangedAction.Remove:
                {
                    var customSegment = CustomSegment;
                    (CustomSegment.DataContext as CustomSegmentModel).IsDirty = true;
                    foreach (FrameworkElement frameworkElement in DataInfo)
                        {
                            customSegment.CustomItemsControl.Items.Add(frameworkElement);
                        }

                        (Sender as CustomSegmentEditViewModel)?.UndoRedoUpdateView(customSegment);
                        break;
                }
            }
        }
    }
}
