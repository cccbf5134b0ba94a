using System.Collections.Generic;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// How a <see cref="WeldalioTableView"/> places its rows for its <see cref="Weldalio.Table.RowRulesType"/>:
    /// how many fit and where each one lies, and which row is under a vertical position.
    /// </summary>
    internal interface ITableRowStrategy
    {
        bool CanExecute();

        /// <summary>Sets the view's row count and fills <paramref name="rows"/> with the rows' places.</summary>
        void CalcRow(List<RowInfo> rows);

        /// <summary>The index of the row under <paramref name="pointY"/>, or -1.</summary>
        int GetSelectIndex(double pointY, List<RowInfo> rows);
    }
}
