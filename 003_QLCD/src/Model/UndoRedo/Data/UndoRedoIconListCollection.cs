/*
 * Undoes and redoes adding or removing custom segments in an icon list. Action says which change
 * was recorded: for Add, Redo puts the segments back into Collection and saves each through the
 * list view model, while Undo takes them out and deletes each one's file; for Remove the two
 * directions swap. Only entries that are CustomSegment with a CustomSegmentModel data context are
 * handled, and any other Action value makes both methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using Q_LCD.Model.SegmentModel;
using Q_LCD.View;
using Q_LCD.ViewModel;

namespace Q_LCD.Model.UndoRedo.Data {
    internal class UndoRedoIconListCollection : IUndoRedo {
        public UndoRedoIconListCollection(object sender, IList<FrameworkElement> collection, IList<FrameworkElement> dataInfo, NotifyCollectionChangedAction action, string name) {
            this.Name = name;
            // A sender that is not an IconDefaultListViewModel is stored as null, so the save
            // calls are skipped while the collection is still changed.
            this.Sender = sender as IconDefaultListViewModel;
            this.Collection = collection;
            this.DataInfo = dataInfo;
            this.Action = action;
        }

        public object Sender { get; }
        public string Name { get; }
        public IList<FrameworkElement> Collection { get; }
        public IList<FrameworkElement> DataInfo { get; }
        public NotifyCollectionChangedAction Action { get; }

        public void Redo() {
            switch (this.Action) {
                case NotifyCollectionChangedAction.Add:
                    foreach (FrameworkElement data in this.DataInfo) {
                        if (data is CustomSegment) {
                            CustomSegment segment = data as CustomSegment;
                            if (segment.DataContext is CustomSegmentModel) {
                                try {
                                    // If the add succeeds and the save throws, the segment stays
                                    // in Collection unsaved; the exception only goes to debug
                                    // output and the loop continues with the next segment.
                                    Collection.Add(segment);
                                    (Sender as IconDefaultListViewModel)?.SaveCustom(segment, null);
                                } catch (Exception e) {
                                    System.Diagnostics.Debug.WriteLine(e.Message);
                                }
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (FrameworkElement data in this.DataInfo) {
                        if (data is CustomSegment) {
                            CustomSegment segment = data as CustomSegment;
                            var segmentModel = segment.DataContext as CustomSegmentModel;
                            if (segmentModel != null) {
                                try {
                                    Collection.Remove(segment);
                                    // The file is deleted only after the removal from Collection
                                    // succeeds; if Remove throws, the file stays. A missing file
                                    // is not an error for File.Delete.
                                    File.Delete(segmentModel.Info.FilePath);
                                } catch (Exception e) {
                                    System.Diagnostics.Debug.WriteLine(e.Message);
                                }
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Undo mirrors Redo with the cases swapped: undoing an Add removes and deletes, undoing a
        /// Remove adds and saves, with the same filters and per-item error handling.
        /// </summary>
        public void Undo() {
            switch (this.Action) {
                case NotifyCollectionChangedAction.Add:
                    foreach (FrameworkElement data in this.DataInfo) {
                        if (data is CustomSegment) {
                            CustomSegment segment = data as CustomSegment;
                            var segmentModel = segment.DataContext as CustomSegmentModel;
                            if (segmentModel != null) {
                                try {
                                    Collection.Remove(segment);
                                    File.Delete(segmentModel.Info.FilePath);
                                } catch (Exception e) {
                                    System.Diagnostics.Debug.WriteLine(e.Message);
                                }
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (FrameworkElement data in this.DataInfo) {
                        if (data is CustomSegment) {
                            CustomSegment segment = data as CustomSegment;
                            if (segment.DataContext is CustomSegmentModel) {
                                try {
                                    Collection.Add(segment);
                                    (Sender as IconDefaultListViewModel)?.SaveCustom(segment, null);
                                } catch (Exception e) {
                                    System.Diagnostics.Debug.WriteLine(e.Message);
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }
}
