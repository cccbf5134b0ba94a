using System.Collections.Generic;
using System.Linq;
using Weldalio.Table;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// The rolling rule: the table's own rows (its custom models' controls) stand first under the
    /// header, each at its own height, and the data rows fill what is left, one row height each.
    /// </summary>
    internal class RollingTableRowStrategy : ITableRowStrategy
    {
        private readonly WeldalioTableView _view;

        public RollingTableRowStrategy(WeldalioTableView view)
        {
            _view = view;
        }

        public bool CanExecute()
        {
            return _view.RowsHighType == RowRulesType.Rolling;
        }

        public void CalcRow(List<RowInfo> rows)
        {
            double availableHeight = _view.ActualHeight - _view.RowHeaderHeight;
            int lastY = _view.RowHeaderHeight;
            _view.CalculateCustomRows(ref availableHeight, ref lastY, _view.CustomModels.ToList());
            rows.Clear();
            while (availableHeight >= _view.RowHeight)
            {
                rows.Add(new RowInfo { RowHeight = _view.RowHeight, RowY = lastY });
                lastY += _view.RowHeight;
                availableHeight -= _view.RowHeight;
            }
            _view.RowCount = rows.Count;
        }

        public int GetSelectIndex(double pointY, List<RowInfo> rows)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                if (pointY >= rows[i].RowY && pointY <= rows[i].RowY + rows[i].RowHeight)
                    return i;
            }
            return -1;
        }
    }
}
