using System.Windows;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// How a <see cref="WeldalioTableView"/> lays its columns out: which header items are on screen and
    /// where, the column visuals that draw them, and which column lies under a point. The view asks
    /// its strategies in order and takes the first whose <see cref="CanExecute"/> accepts it.
    /// </summary>
    internal interface ITableColumnStrategy
    {
        bool CanExecute(WeldalioTableView view);

        /// <summary>The number of column visuals; setting it adds or removes visuals at the end.</summary>
        int ColumnCount { get; set; }

        TableColumnInfo CalculateColumnInfo(WeldalioTableView view, int frozenColumnCount);

        int GetColumnsVisualCount();

        ColumnVisual GetColumnVisual(int index, string areaKey = "");

        InternalModule.ViewCalculator.SelectColumnInfo GetCurSelectColumn(double pointX);

        /// <summary>The part of the view that the area's rows take (the whole view for the main area).</summary>
        Rect GetSelectAreaRect(string areaKey);

        /// <summary>Blanks every column visual.</summary>
        void ClearData();
    }
}
