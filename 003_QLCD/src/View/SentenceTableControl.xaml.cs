/*
 * Code-behind for a user control holding a DataGrid, with one event handler that commits grid
 * edits.
 */
using System;
using System.Windows.Controls;

namespace Q_LCD.View
{
    /// <summary>
    /// SentenceTableControl.xaml 的交互逻辑
    /// </summary>
    public partial class SentenceTableControl : UserControl
    {
        public SentenceTableControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Commits the current grid edit as soon as a combo box drop-down closes, without waiting
        /// for the cell to lose focus.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            SentenceDataGrid.CommitEdit();
        }
    }
}
