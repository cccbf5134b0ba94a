using System.Collections.Generic;
using System.Windows.Input;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// A column of a paint grid being dragged to another place (DragFinished once it is dropped)
    /// or given another width by its header splitter.
    /// </summary>
    public class ColumnArgs : DataGridBaseEventArgs
    {
        public ColumnArgs(Field field, int columnIndex)
        {
            Field = field;
            ColumnIndex = columnIndex;
        }

        public Field Field { get; }

        public int ColumnIndex { get; }

        public bool DragFinished { get; set; }

        public int ColumnWidth { get; set; }
    }

    /// <summary>
    /// The cursor a grid or one of its functions asks the grid to show.
    /// </summary>
    public class GridCursorArgs : DataGridBaseEventArgs
    {
        public GridCursorArgs(Cursor cursor)
        {
            Cursor = cursor;
        }

        public Cursor Cursor { get; }
    }

    /// <summary>
    /// The mouse over a grid's row: the row's security, its cells by field id and the point in the grid.
    /// </summary>
    public class MouseMoveArgs : DataGridBaseEventArgs
    {
        public MouseMoveArgs(Security security, Dictionary<uint, IPaintGridCellModel> cellModels, System.Windows.Point point)
        {
            SelectedSecurity = security;
            CurrentSecCellModelDic = cellModels;
            MousePoint = point;
        }

        public Security SelectedSecurity { get; }

        public Dictionary<uint, IPaintGridCellModel> CurrentSecCellModelDic { get; }

        public System.Windows.Point MousePoint { get; }
    }

    /// <summary>
    /// The securities now selected in a grid and the row index the selection begins at (a
    /// security may stand in more than one row).
    /// </summary>
    public class SelectedSecuritiesArgs : DataGridBaseEventArgs
    {
        public SelectedSecuritiesArgs(List<Security> selectedSecurities, int selectedBeginIndex)
        {
            SelectedSecurities = selectedSecurities;
            SelectedBeginIndex = selectedBeginIndex;
        }

        public List<Security> SelectedSecurities { get; }

        public int SelectedBeginIndex { get; }
    }

    /// <summary>
    /// A security whose quotation page the grid's user asked for (a double click or Enter).
    /// </summary>
    public class QuotationPageSecurityArgs : DataGridBaseEventArgs
    {
        public QuotationPageSecurityArgs(Security selectedSecurity)
        {
            SelectedSecurity = selectedSecurity;
        }

        public Security SelectedSecurity { get; }
    }

    /// <summary>
    /// A column to sort the grid by: whether a click on the current sort column turns its
    /// direction round, and whether the list starts again from its first row.
    /// </summary>
    public class ColumnSortArgs : DataGridBaseEventArgs
    {
        public ColumnSortArgs(Field sortField, bool isChangeSortOrderType, bool isResetOrderBegin)
        {
            SortField = sortField;
            IsChangeSortOrderType = isChangeSortOrderType;
            IsResetOrderBegin = isResetOrderBegin;
        }

        public Field SortField { get; }

        public bool IsChangeSortOrderType { get; }

        public bool IsResetOrderBegin { get; }
    }

    /// <summary>
    /// Asks the grid to request its securities again, keeping SelectedSecurity selected (none:
    /// the current selection, else the first row).
    /// </summary>
    public class RequestSecuritiesArgs : DataGridBaseEventArgs
    {
        public Security SelectedSecurity { get; set; }
    }

    /// <summary>
    /// The selected securities to show on the multi-stock page in a grid of Number charts (4, 9, 16
    /// or 25).
    /// </summary>
    public class MultiStockPageArgs : DataGridBaseEventArgs
    {
        public MultiStockPageArgs(int number)
        {
            Number = number;
        }

        public int Number { get; }
    }
}
