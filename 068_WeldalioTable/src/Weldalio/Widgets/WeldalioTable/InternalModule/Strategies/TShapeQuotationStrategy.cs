using System;
using System.Windows;
using SelectColumnInfo = Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// The mirrored T-shaped quotation (<see cref="WeldalioTableDisplayStyle.TShapeQuotationReverse"/>):
    /// the plain layout read from the right edge, so the first (frozen) columns stand on the right
    /// and the others run leftwards, as the table's horizontal scroll bar runs mirrored.
    /// </summary>
    internal class TShapeQuotationStrategy : DefaultTableColumnStrategy
    {
        public TShapeQuotationStrategy(WeldalioTableView view) : base(view)
        {
        }

        public override bool CanExecute(WeldalioTableView view)
        {
            return view.IsExistStyle(WeldalioTableDisplayStyle.TShapeQuotationReverse);
        }

        public override TableColumnInfo CalculateColumnInfo(WeldalioTableView view, int frozenColumnCount)
        {
            var info = base.CalculateColumnInfo(view, frozenColumnCount);
            foreach (var column in info.ListColumnWidthInfo)
            {
                column.StartX = view.ActualWidth - column.StartX - column.Width;
            }
            info.StartX = Math.Max(0, view.ActualWidth - info.VisbleColumnWidth);
            info.EndX = view.ActualWidth;
            return info;
        }

        public override SelectColumnInfo GetCurSelectColumn(double pointX)
        {
            var info = CurrentColumnInfo;
            var selectColumn = new SelectColumnInfo();
            if (info == null)
                return selectColumn;
            for (int i = 0; i < info.ListColumnWidthInfo.Count && i < info.ListCurrentDisplayHeaderItems.Count; i++)
            {
                var column = info.ListColumnWidthInfo[i];
                if (pointX >= column.StartX && pointX < column.StartX + column.Width)
                {
                    selectColumn.IDDtos = info.ListCurrentDisplayHeaderItems[i];
                    // The mirrored column's resize edge is its left one.
                    selectColumn.IsOnBoundary = pointX - column.StartX <= 5;
                    return selectColumn;
                }
            }
            return selectColumn;
        }
    }
}
