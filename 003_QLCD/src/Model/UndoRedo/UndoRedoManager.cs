/*
 * Keeps the undo and redo history as two stacks of IUndoRedo records, with the newest record last
 * in each list. Add pushes a record, drops the redo history and trims to the limit; Undo and Redo
 * move the newest record from one list to the other and run it. Both lists are
 * RangeObservableCollections rebuilt with Clear and AddRange, so bound views get Reset
 * notifications.
 */
using System.Collections.Generic;
using System.Linq;
using Q_LCD.Model.UndoRedo.Data;

namespace Q_LCD.Model.UndoRedo
{
    public class UndoRedoManager
    {
        private RangeObservableCollection<IUndoRedo> _undoList;
        private RangeObservableCollection<IUndoRedo> _redoList;
        private int? _maxLimit;

        public void Add(IUndoRedo instance)
        {
            if (instance == null)
            {
                throw new System.ArgumentNullException("instance");
            }

            UndoList.Add(instance);
            // Any new record makes the redone branch invalid, so the redo history is cleared.
            RedoList.Clear();

            TrimUndoList();
        }

        public int? MaximumUndoLimit
        {
            get
            {
                return _maxLimit;
            }
            set
            {
                // Negative limits are rejected; null or zero mean no limit, since the trim then
                // returns early.
                if (value.HasValue && value.Value < 0)
                {
                    throw new System.ArgumentOutOfRangeException("value");
                }

                _maxLimit = value;

                TrimUndoList();
            }
        }

        private void TrimUndoList()
        {
            if (!_maxLimit.HasValue || _maxLimit.Value <= 0)
            {
                return;
            }
            // Oldest records sit at index 0. Example: a limit of 100 with 101 records removes one,
            // the oldest.
            while (_maxLimit.Value < UndoList.Count)
            {
                UndoList.RemoveAt(0);
            }
        }

        public bool CanUndo
        {
            get
            {
                return UndoList.Count > 0;
            }
        }

        public bool CanRedo
        {
            get
            {
                return RedoList.Count > 0;
            }
        }

        public void ClearAll()
        {
            UndoList.Clear();
            RedoList.Clear();
        }

        /// <summary>
        /// Holds the last record passed to Undo or Redo; Add and ClearAll leave it as is.
        /// </summary>
        public IUndoRedo UndoRedoData { get; private set; }

        public void Undo()
        {
            if (UndoList.Count <= 0)
            {
                return;
            }

            IUndoRedo instance = UndoList.Last();
            // The record leaves UndoList before its Undo runs, so if that call throws, it is in
            // neither list.
            UndoList.RemoveAt(UndoList.Count-1);
            List<IUndoRedo> redoList = RedoList.ToList();
            redoList.Add(instance);
            List<IUndoRedo> undoList = UndoList.ToList();
            instance.Undo();
            UndoRedoData = instance;
            UpdateRedoList(redoList);
            UpdateUndoList(undoList);
        }

        public void Redo()
        {
            if (RedoList.Count <= 0)
            {
                return;
            }

            IUndoRedo instance = RedoList.Last();
            List<IUndoRedo> undoList = UndoList.ToList();
            undoList.Add(instance);
            RedoList.RemoveAt(RedoList.Count - 1);
            List<IUndoRedo> redoList = RedoList.ToList();
            instance.Redo();
            UndoRedoData = instance;
            UpdateRedoList(redoList);
            UpdateUndoList(undoList);
        }

        /// <summary>
        /// Clear raises one Reset; AddRange adds without per-item events and raises a second Reset
        /// only when the new contents are non-empty.
        /// </summary>
        private void UpdateRedoList(IEnumerable<IUndoRedo> redoList)
        {
            RedoList.Clear();
            RedoList.AddRange(redoList);
        }

        private void UpdateUndoList(IEnumerable<IUndoRedo> undoList)
        {
            UndoList.Clear();
            UndoList.AddRange(undoList);
        }

        public RangeObservableCollection<IUndoRedo> UndoList
        {
            // Each list is created on first access.
            get { return _undoList ?? (_undoList = new RangeObservableCollection<IUndoRedo>()); }
            private set { _undoList = value; }
        }

        public RangeObservableCollection<IUndoRedo> RedoList
        {
            get { return _redoList ?? (_redoList = new RangeObservableCollection<IUndoRedo>()); }
            private set { _redoList = value; }
        }
    }
}
