/*
 * Records a batch of DataGrid columns being shown or hidden; the flag gives the direction of the
 * recorded change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Q_LCD.Model.UndoRedo.Data
{
    /// <summary>
    /// 集合
    /// DataGrid DataGridExpander.AnimationTransitions ExpendAnimationTransitions 使用沒有問題
    /// </summary>
    internal class UndoRedoDataGridColumnVisibilityData : IUndoRedo
    {

        private readonly IList<DataGridColumn> _elements;
        /// <summary>
        /// True means the change showed the columns: Redo sets Visible and Undo sets Collapsed;
        /// false swaps the two. Collapsed columns take no layout space.
        /// </summary>
        private readonly bool _isVisibility;
        public UndoRedoDataGridColumnVisibilityData(object sender,
            IList<DataGridColumn> elements, bool isVisibility,
            string name)
        {
            Name = name;
            Sender = sender;
         _elements = elements;
            _isVisibility = isVisibility;
        }

        public string Name { get; }
        public object Sender { get; }
           public void Redo()
        {
            IList<DataGridColumn> columns = _elements;
            bool isVisibility = _isVisibility;
            foreach (DataGridColumn dataGridColumn in columns)
            {
                dataGridColumn.Visibility = isVisibility ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void Undo()
        {
            IList<DataGridColumn> columns = _elements;
            bool isVisibility = _isVisibility;
            foreach (DataGridColumn dataGridColumn in columns)
            {
                // Undo does not keep each column's earlier value; it sets every column to the
                // opposite of the recorded state.
                dataGridColumn.Visibility = isVisibility ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
