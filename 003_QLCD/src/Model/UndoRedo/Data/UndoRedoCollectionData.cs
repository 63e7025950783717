/*
 * Replays a recorded collection-change event against an IList: Redo performs the change again and
 * Undo reverses it, choosing a helper by the event's Action. Only Add, Remove and Move are
 * handled; Replace and Reset do nothing in either direction. The helpers find items by value and
 * use the event's starting indices, so the list must be in the state the event described, and its
 * items should be distinct, since removal by value takes the first match.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;

namespace Q_LCD.Model.UndoRedo.Data
{
    /// <summary>
    /// 集合
    /// </summary>
    internal class UndoRedoCollectionData : IUndoRedo
    {

    
        private readonly IList _collection;
        /// <summary>
        /// The event arguments are kept as recorded; their item lists and indices drive both
        /// directions.
        /// </summary>
        private readonly NotifyCollectionChangedEventArgs _collectionEventArg;
        public UndoRedoCollectionData(object sender, IList collection, NotifyCollectionChangedEventArgs collectionEventArg,
            string name)
        {
            Sender = sender;
            _collection = collection;
            _collectionEventArg = collectionEventArg;
            Name = name;
        }

        public object Sender { get; }
        public string Name { get;  }
        public void Redo()
        {
            IList collection = _collection;
           NotifyCollectionChangedEventArgs collectionEventArg = _collectionEventArg;

            switch (collectionEventArg.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    RedoAddCollection(collection, collectionEventArg);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RedoRemoveCollection(collection, collectionEventArg);
                    break;
                case NotifyCollectionChangedAction.Move:
                    RedoMoveCollection(collection, collectionEventArg);
                    break;
            }
        }

        public void Undo()
        {
            IList collection = _collection;
            NotifyCollectionChangedEventArgs collectionEventArg = _collectionEventArg;
            switch (collectionEventArg.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    UndoAddCollection(collection, collectionEventArg);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    UndoRemoveCollection(collection, collectionEventArg);
                    break;
                case NotifyCollectionChangedAction.Move:
                    UndoMoveCollection(collection, collectionEventArg);
                    break;
            }
        }

        /// <summary>
        /// Removes each added item by value; NewStartingIndex is not needed here.
        /// </summary>
        private void UndoAddCollection(IList collection, NotifyCollectionChangedEventArgs collectionEventArg)
        {
            foreach (object overItem in collectionEventArg.NewItems)
            {
                collection.Remove(overItem);
            }
        }

        /// <summary>
        /// Puts removed items back from OldStartingIndex on, one after another; removing first
        /// keeps an item from appearing twice. Example: OldItems [B] at index 1 with the list [A,
        /// C] gives [A, B, C].
        /// </summary>
        private void UndoRemoveCollection(IList collection, NotifyCollectionChangedEventArgs collectionEventArg)
        {
            int index = collectionEventArg.OldStartingIndex;
            foreach (object dragOverItem in collectionEventArg.OldItems)
            {
                collection.Remove(dragOverItem);
                collection.Insert(index, dragOverItem);
                index++;
            }
        }

        /// <summary>
        /// Moves the item back to where it started. Example: B moved from 1 to 2 in [A, B, C] left
        /// [A, C, B]; removing B gives [A, C] and inserting at 1 gives [A, B, C].
        /// </summary>
        private void UndoMoveCollection(IList collection, NotifyCollectionChangedEventArgs collectionEventArg)
        {
            int index = collectionEventArg.OldStartingIndex;
            foreach (object dragOverItem in collectionEventArg.NewItems)
            {
                collection.Remove(dragOverItem);
                collection.Insert(index, dragOverItem);
                index++;
            }
        }

        /// <summary>
        /// Inserts at the recorded NewStartingIndex instead of appending, so the item returns to
        /// its original position; any copy already present is removed first.
        /// </summary>
        private void RedoAddCollection(IList collection, NotifyCollectionChangedEventArgs collectionEventArg)
        {
            int index = collectionEventArg.NewStartingIndex;
            foreach (object overItem in collectionEventArg.NewItems)
            {
                collection.Remove(overItem);
                collection.Insert(index, overItem);
                index++;
            }
        }

        private void RedoRemoveCollection(IList collection, NotifyCollectionChangedEventArgs collectionEventArg)
        {
            foreach (object dragOverItem in collectionEventArg.OldItems)
            {
                collection.Remove(dragOverItem);
            }
        }

        /// <summary>
        /// Same trace as the undo, reversed: [A, B, C] with B moved from 1 to 2 becomes [A, C] and
        /// then [A, C, B].
        /// </summary>
        private void RedoMoveCollection(IList collection, NotifyCollectionChangedEventArgs collectionEventArg)
        {
            int index = collectionEventArg.NewStartingIndex;
            foreach (object dragOverItem in collectionEventArg.OldItems)
            {
                collection.Remove(dragOverItem);
                collection.Insert(index, dragOverItem);
                index++;
            }
        }

    }
}
