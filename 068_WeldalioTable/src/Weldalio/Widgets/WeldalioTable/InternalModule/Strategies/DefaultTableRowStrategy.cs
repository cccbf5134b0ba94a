using System;
using System.Collections.Generic;
using Weldalio.Table;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// Rows of equal height under the header, as many as fit below one row's height (at least one).
    /// The view's grid-line pass spreads the spare pixels over the rows for the equal-rows rule.
    /// </summary>
    internal class DefaultTableRowStrategy : ITableRowStrategy
    {
        private readonly WeldalioTableView _view;

        public DefaultTableRowStrategy(WeldalioTableView view)
        {
            _view = view;
        }

        public bool CanExecute()
        {
            return _view.RowsHighType != RowRulesType.Rolling;
        }

        public void CalcRow(List<RowInfo> rows)
        {
            _view.RowCount = Math.Max(1, (int)((_view.ActualHeight - _view.RowHeight) / _view.RowHeight));
            rows.Clear();
            int rowY = _view.RowHeaderHeight;
            for (int i = 0; i < _view.RowCount; i++)
            {
                rows.Add(new RowInfo { RowHeight = _view.RowHeight, RowY = rowY });
                rowY += _view.RowHeight;
            }
        }

        public int GetSelectIndex(double pointY, List<RowInfo> rows)
        {
            // A first guess from the plain row height, which CheckRowIndex walks to the real band.
            int guess = (int)((pointY - _view.RowHeaderHeight) / _view.RowHeight);
            return _view.CheckRowIndex(pointY, guess);
        }
    }
}
