/*
 * Generic undo/redo record for items added to or removed from an IList<T>. For an Add record, Redo
 * adds the stored items again and Undo removes them; a Remove record works the other way round.
 * Any other action leaves the collection unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Q_LCD.Model.UndoRedo.Data
{
    /// <summary>
    /// 集合
    /// </summary>
    internal class UndoRedoCollectionModel<T> : IUndoRedo
    {
        public UndoRedoCollectionModel(object sender,IList<T> collection, IList<T> dataInfo, NotifyCollectionChangedAction action, string name)
        {
            Name = name;
            Sender = sender;
            Collection = collection;
            DataInfo = dataInfo;
            Action = action;
        }

        public object Sender { get; }
        public string Name { get; }
        public IList<T> Collection { get; }
        /// <summary>
        /// DataInfo holds the items that were added or removed, applied in their stored order.
        /// </summary>
        public IList<T> DataInfo { get; }
        public NotifyCollectionChangedAction Action { get; }
        public void Redo()
        {
            switch (Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (T value in DataInfo)
                    {
                       Collection.Add(value);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (T value in DataInfo)
                    {
                        // Remove by value drops only the first equal item.
                        Collection.Remove(value);
                    }
                    break;
            }
        }

        public void Undo()
        {
            switch (Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (T value in DataInfo)
                    {
                       Collection.Remove(value);
                    }
                    break;
                // Restoring a removal goes through Add, so on a list the items reappear at the end
                // rather than at their former indices.
                case NotifyCollectionChangedAction.Remove:
                    foreach (T value in DataInfo)
                    {
                        Collection.Add(value);
                    }
                    break;
            }
        }
    }
}
