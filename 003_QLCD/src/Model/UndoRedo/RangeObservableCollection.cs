using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace Q_LCD.Model.UndoRedo
{
    /// <summary>
    /// Provides a collection with range functionality. That is:
    /// - An event is fired everytime the collection changes that contains all the changed items.
    /// - Items added/removed will not produce individual notification events for the individual items
    /// (however all changed items will be included when a the event is fired).
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// While true, OnCollectionChanged drops events, so bulk adds and removes raise one Reset
        /// instead of one event per item.
        /// </summary>
        private bool _suppressNotifications = false;
        private Dispatcher _dispatcher;
        #region Constructors
        /// <summary>
        /// Constructs a new collection from the current dispather.
        /// </summary>
        public RangeObservableCollection()
        {
            // Captures the dispatcher of the constructing thread; later notifications are
            // marshalled back to it.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion

        #region Prublic Methods
        /// <summary>
        /// Adds the elements of the specified collection to the end of the ObservableCollection(Of T).
        /// </summary>
        /// <param name="list"></param>
        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            // The flag must be cleared again before the Reset below, otherwise that Reset is
            // swallowed too. An exception mid-loop leaves it set.
            _suppressNotifications = true;

            foreach (T item in list)
            {
                Add(item);
            }
            _suppressNotifications = false;

            // Count() enumerates the list a second time, so a one-shot enumerable can be consumed
            // already and suppress the Reset. An empty list raises nothing.
            if (list.Count() > 0)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Hides the single-item Remove for sequences; items not present are skipped by the base
        /// Remove.
        /// </summary>
        public void Remove(IEnumerable<T> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            _suppressNotifications = true;

            foreach (T item in list)
            {
                base.Remove(item);
            }
            _suppressNotifications = false;

            if (list.Count() > 0)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressNotifications)
            {
                // On the owning thread the event fires directly; from any other thread it is sent
                // synchronously at DataBind priority.
                if (_dispatcher != null && _dispatcher.CheckAccess())
                    base.OnCollectionChanged(e);
                else
                    _dispatcher.Invoke(DispatcherPriority.DataBind, (SendOrPostCallback)((_) => base.OnCollectionChanged(e)), e);
            }
        } 

        #endregion
    }
}
