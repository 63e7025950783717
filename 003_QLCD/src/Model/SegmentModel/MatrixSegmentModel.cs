/*
 * Grid of path segment cells keyed by (column, row) tuples, 5 columns by 7 rows by default. The
 * constructor fills every cell through Initialize. After that, changing ColumnCount or RowCount
 * adds or removes only the affected cells before the new count is stored, which keeps the
 * dictionary in step with both counts. The indexer reads or replaces existing cells but never
 * creates new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Q_LCD.Model.SegmentModel
{
    internal class MatrixSegmentModel : AbstractSegmentModel
    {
        #region Propertise

        public Dictionary<Tuple<int, int>, PathSegmentModel> PathModels { get; set; }

        public PathSegmentModel this[int x, int y]
        {
            get
            {
                // A missing coordinate, such as (5, 0) in a 5-column grid, gives null instead of
                // throwing.
                if (!this.PathModels.ContainsKey(Tuple.Create(x, y)))
                    return null;

                return this.PathModels[Tuple.Create(x, y)];
            }
            set
            {
                var tuple = Tuple.Create(x, y);

                // A coordinate not already in the grid is ignored, so the grid's shape can only
                // change through ColumnCount and RowCount.
                if (!this.PathModels.ContainsKey(tuple))
                    return;

                this.PathModels[tuple] = value;
                // "Item[]" is the property name WPF bindings use for indexers, so every indexed
                // binding refreshes.
                this.RaisePropertyChanged("Item[]");
            }
        }

        private int _columnCount = 5;

        public int ColumnCount
        {
            get { return this._columnCount; }
            set
            {
                if (this._columnCount == value) return;

                // Called before the field is updated, with the old count passed in explicitly; the
                // row loop reads the current RowCount.
                ColumnValueChange(value, this._columnCount);

                this._columnCount = value;
                this.RaisePropertyChanged("ColumnCount");
            }
        }

        private int _rowCount = 7;
        public int RowCount
        {
            get { return this._rowCount; }
            set
            {
                if (this._rowCount == value) return;

                RowValueChange(value, this._rowCount);

                this._rowCount = value;
                this.RaisePropertyChanged("RowCount");
            }
        }
        #endregion

        #region Constructor

        public MatrixSegmentModel()
        {
            this.PathModels = new Dictionary<Tuple<int, int>, PathSegmentModel>();
            Initialize(this._columnCount, this._rowCount);
        }
        #endregion

        #region Method

        /// <summary>
        /// Adds one cell for each (i, j) pair, named X{i}Y{j} with this grid as Parent.
        /// Dictionary.Add throws on a duplicate key, so calling this again over coordinates that
        /// already exist fails.
        /// </summary>
        public void Initialize(int xCount, int yCount)
        {
            for (int i = 0; i < xCount; i++)
            {
                for (int j = 0; j < yCount; j++)
                {
                    this.PathModels.Add(Tuple.Create(i, j), new PathSegmentModel()
                    {
                        Name = $"X{i}Y{j}",
                        Parent = this
                    });
                }
            }
        }
        private void ColumnValueChange(int newValue, int oldValue)
        {
            if (newValue == oldValue) return;

            // 如果新值小於舊值就刪除X軸下的Y值集合
            if (newValue < oldValue)
            {
                // Shrinking from 5 to 3 columns removes every key in column 3 or 4, across all
                // rows. The keys are copied with ToList first because the dictionary cannot be
                // changed while it is being enumerated.
                var removes = this.PathModels.Where(x => x.Key.Item1 >= newValue)
                                             .Select(x => x.Key).ToList();

                foreach (var item in removes)
                {
                    this.PathModels.Remove(item);
                }

            }
            else
            {
                // Growing from 5 to 7 columns adds columns 5 and 6 for each of the current
                // RowCount rows and leaves cells in existing columns untouched.
                var sX = oldValue;
                var cX = newValue - oldValue;
                var cY = this.RowCount;
                // 如果新值大於舊值，那就加X軸平行的Y值集合
                for (var i = 0; i < cX; i++)
                {
                    for (var j = 0; j < cY; j++)
                    {
                        this.PathModels.Add(Tuple.Create(sX + i, j), new PathSegmentModel()
                        {
                            Name = $"X{sX + i}Y{j}",
                            Parent = this
                        });
                    }
                }
            }

        }

        private void RowValueChange(int newValue, int oldValue)
        {
            if (newValue == oldValue) return;

            // 如果新值小於舊值就刪除y軸下的x值集合
            if (newValue < oldValue)
            {
                // Same removal as for columns but by row index: going from 7 to 5 rows removes
                // rows 5 and 6 in every column.
                var removes = this.PathModels.Where(x => x.Key.Item2 >= newValue)
                                             .Select(x => x.Key).ToList();

                foreach (var item in removes)
                {
                    this.PathModels.Remove(item);
                }

            }
            else
            {
                var sY = oldValue;
                // Growing from 7 to 9 rows adds rows 7 and 8 in every current column, with names
                // such as X0Y7 and X0Y8.
                var cY = Math.Abs(newValue - oldValue);
                var cX = this.ColumnCount;
                // 如果新值大於舊值，那就加Y軸平行的X值集合
                for (var i = 0; i < cX; i++)
                {
                    for (var j = 0; j < cY; j++)
                    {
                        this.PathModels.Add(Tuple.Create(i, sY + j), new PathSegmentModel()
                        {
                            Name = $"X{i}Y{sY + j}",
                            Parent = this
                        });
                    }
                }
            }
        }
        #endregion
    }
}
